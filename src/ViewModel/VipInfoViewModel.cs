/*
 * Exposes the signed-in user and two mutually exclusive VIP flags, both set once in the
 * constructor from the current account's VIP type.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Netpower.AppBase;
using Netpower.Models.App;

namespace GIF.Client.ViewModel
{
    public partial class VipInfoViewModel : ObservableObject
    {
        [ObservableProperty]
        private User _userInfo;

        //永久VIP
        [ObservableProperty]
        private bool lifeTimeVip;
        //付费VIP
        [ObservableProperty]
        private bool limitTimeVip;
        public VipInfoViewModel()
        {
            UserInfo = AppManager.Current.Account.User;
            // ShuangDan sets the lifetime flag and any other type sets the limited flag, so
            // exactly one flag is true.
            if (AppManager.Current.Account.User.VipType == VipType.ShuangDan)
            {
                LimitTimeVip = false;
                LifeTimeVip = true;
            }
            else
            {
                LimitTimeVip = true;
                LifeTimeVip = false;
            }
        }

    }
}
