/*
 * Holds the enable and checked flags for the left menu's tool buttons and toggles the center
 * view's editing modes. Each of the text, crop (Scrop), speed and pen commands flips one mode flag
 * on the center view model. Entering a mode turns off the Can flags of the other modes among text,
 * crop and speed, with pen turning off all three. Leaving a mode turns them back on. The text,
 * crop and pen commands also stop playback, switch the speed-rate controls and clear overlays.
 * These flags are shared through App.Locator, so GifText.CloseAddText can also re-enable CanSpeed
 * and CanCrop.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using GIF.Client.Utility;
using System.Windows;
using GIF.Client.View;

namespace GIF.Client.ViewModel
{
    /// <summary>
    /// 左侧主菜单视图模型
    /// </summary>
    public class LeftViewModel : ViewModelBase
    {
        #region 字段及属性
        /// <summary>
        /// Text, crop and speed buttons start disabled and only become enabled when these flags are
        /// set; the pen button alone starts enabled.
        /// </summary>
        bool canText = false;
        public bool CanText
        {
            get { return canText; }
            set { Set(ref canText, value); }
        }

        bool canCrop = false;
        public bool CanCrop
        {
            get { return canCrop; }
            set { Set(ref canCrop, value); }
        }

        bool canSpeed = false;
        public bool CanSpeed
        {
            get { return canSpeed; }
            set { Set(ref canSpeed, value); }
        }



        /// <summary>
        /// Mirrors the pen button's checked state; PenCommand sets it together with Center.AddPen.
        /// </summary>
        bool penChecked = false;
        public bool PenChecked
        {
            get { return penChecked; }
            set { Set(ref penChecked, value); }
        }

        bool canPen = true;
        public bool CanPen
        {
            get { return canPen; }
            set 
            { 
                Set(ref canPen, value); 
            }
        }




        #endregion

        #region 左侧按钮菜单
        public RelayCommand TextCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Playback is stopped before either branch, so both entering and leaving text
                    // mode work on a still frame.
                    App.Locator.Center.Stop();
                    // The mode flag on the center view model decides the direction of the toggle:
                    // when it is set, this press leaves text mode.
                    if (App.Locator.Center.AddText)
                    {
                        App.Locator.Center.AddText = false;
                        App.Locator.Center.CanEnabledSpeedRate();

                        // Leaving by this button discards uncommitted text overlays without
                        // combining them into the image.
                        App.Locator.GifText.ClearCustomDrag();
                        CanSpeed = true;

                        CanCrop = true;

                        return;
                    }

                    App.Locator.Center.AddText = true;
                    App.Locator.Center.NoEnabledSpeedRate();
                    CanSpeed = false;
                    CanCrop = false;
                });
            }
        }

        public RelayCommand ScropCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.Locator.Center.Stop();
                    // When crop mode is active, the crop view is closed and its drag overlays
                    // cleared before speed and text are re-enabled and the mode flag is dropped.
                    if (App.Locator.Center.AddScrop)
                    {
                        App.Locator.GifScrop.CloseScrop();
                        App.Locator.GifScrop.ClearCustomDrag();
                        App.Locator.Left.CanSpeed = true;
                        App.Locator.Left.CanText = true;
                        App.Locator.Center.AddScrop = false;
                        App.Locator.Center.CanEnabledSpeedRate();
                        return;
                    }
                    App.Locator.Center.AddScrop = true;
                    App.Locator.Center.NoEnabledSpeedRate();

                    // Entering crop mode loads the crop view after the speed-rate controls are
                    // disabled.
                    App.Locator.GifScrop.Load();
                    CanSpeed = false;
                    CanText = false;
                });
            }
        }

        public RelayCommand SpeedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Unlike the other modes, speed mode neither stops playback nor changes the
                    // speed-rate controls.
                    if(App.Locator.Center.AddSpeed)
                    {
                        App.Locator.Center.AddSpeed = false;
                        CanCrop = true;
                        CanText = true;
                        return;
                    }
                    App.Locator.Center.AddSpeed = true;
                    CanCrop = false;
                    CanText = false;
                });
            }
        }


        public RelayCommand PenCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.Locator.Center.Stop();
                    // Leaving pen mode also clears the text overlays and re-enables text, speed
                    // and crop together.
                    if (App.Locator.Center.AddPen)
                    {
                        App.Locator.Center.AddPen = false;
                        PenChecked = false;
                        App.Locator.Center.CanEnabledSpeedRate();
                        // 清空文本
                        App.Locator.GifText.ClearCustomDrag();
                        //结束绘制
                        CanText = true;
                        CanSpeed = true;
                        CanCrop = true;
                        return;
                    }

                    //选中
                    App.Locator.Center.AddPen = true;
                    PenChecked = true;
                    //准备绘制
                    App.Locator.Center.AddPen = true;
                    // Entering pen mode disables the speed-rate controls and every other tool
                    // button except pen itself.
                    App.Locator.Center.NoEnabledSpeedRate();
                    CanSpeed = false;
                    CanCrop = false;
                    CanText = false;
                });
            }
        }



         

        #endregion

    }
}
