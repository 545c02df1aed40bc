/*
 * Holds the preview area's shared state: whether playback runs, which editing mode (text, crop,
 * speed, pen) is open, the speed rate and whether it may change, and a busy flag that other view
 * models set around long work. Play and Stop forward to the bottom frame strip. The rate stays
 * locked while playing or while text overlays exist.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GIF.Client.Utility;
using GIF.Client.View;
using HandyControl.Controls;
using System.Windows;

namespace GIF.Client.ViewModel
{
    public class CenterViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否正在播放
        /// </summary>
        private bool isPlaying;

        public bool IsPlaying
        {
            get { return isPlaying; }
            set { this.Set(ref isPlaying, value); }
        }


        /// <summary>
        /// 播放
        /// </summary>
        public RelayCommand PlayCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // IsPlaying is set before Bottom.Play selects the first frame, because the
                    // frame selection setter reads it to keep the rate locked.
                    NoEnabledSpeedRate();
                    IsPlaying = true;
                    App.Locator.FrameInfoIndex = 1;
                    App.Locator.Bottom.Play();
                });
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public RelayCommand StopCommand
        {
            get
            {
                return new RelayCommand(Stop);
            }
        }


        public void Stop()
        {
            // Checks the rate lock before IsPlaying is cleared; that check reads only the text
            // overlays.
            CanEnabledSpeedRate();
            IsPlaying = false;
            App.Locator.Bottom.Stop();
        }


        private bool addText;

        public bool AddText
        {
            get { return addText; }
            set { Set(ref addText, value); }
        }


        private bool addScrop;

        public bool AddScrop
        {
            get { return addScrop; }
            set { Set(ref addScrop, value); }
        }

        private bool addSpeed;

        public bool AddSpeed
        {
            get { return addSpeed; }
            set { Set(ref addSpeed, value); }
        }

        private bool addPen;

        public bool AddPen
        {
            get { return addPen; }
            set { Set(ref addPen, value); }
        }


        /// <summary>
        /// 5 is also the value NoEnabledSpeedRate restores when playback starts.
        /// </summary>
        private double rateValue =5;

        public double RateValue
        {
            get { return rateValue; }
            set { Set(ref rateValue, value); }
        }

        private bool canChangeRate = true;

        public bool CanChangeRate
        {
            get { return canChangeRate; }
            set { Set(ref canChangeRate, value); }
        }

        /// <summary>
        /// Resets the rate to its default and locks it for playback.
        /// </summary>
        public void NoEnabledSpeedRate()
        {
            RateValue = 5;
            CanChangeRate = false;
        }

        /// <summary>
        /// Keeps the rate locked while any text drag item exists; otherwise unlocks it.
        /// </summary>
        internal void CanEnabledSpeedRate()
        {
            if (App.Locator.GifText.CustomDragModels.Count>0)
            {
                CanChangeRate = false;
                return;
            }
            CanChangeRate = true;
        }

        private bool waiting;

        public bool Waiting
        {
            get { return waiting; }
            set { Set(ref waiting, value); }
        }

    }
}
