// Stand-in for the maker's account and payment service (Netpower.AppBase): the user is not VIP and the goods
// window shows nothing and buys nothing; only a caller setting these plain properties changes that.
using System.Windows;
using Netpower.AppBase.Common;
using Netpower.Models.App;

namespace Netpower.AppBase
{
    /// <summary>
    /// Entry point to the account and payment services.
    /// </summary>
    public class AppManager
    {
        /// <summary>
        /// The one instance.
        /// </summary>
        public static AppManager Current { get; } = new AppManager();

        /// <summary>
        /// Signed-in account.
        /// </summary>
        public AccountService Account { get; } = new AccountService();

        /// <summary>
        /// Purchases.
        /// </summary>
        public PaymentService Payment { get; } = new PaymentService();
    }

    /// <summary>
    /// Holds the signed-in user.
    /// </summary>
    public class AccountService
    {
        /// <summary>
        /// The user; not VIP.
        /// </summary>
        public User User { get; } = new User();
    }

    /// <summary>
    /// Opens goods (purchase) windows.
    /// </summary>
    public class PaymentService
    {
        /// <summary>
        /// What OpenCustomGoodsWindow returns; false (nothing bought).
        /// </summary>
        public bool GoodsWindowResult { get; set; }

        /// <summary>
        /// Would show the goods window of the given view and view model; shows nothing and returns
        /// GoodsWindowResult (true means something was bought).
        /// </summary>
        public bool OpenCustomGoodsWindow<TView, TViewModel>(Window owner, GoodsWindowSettings settings)
        {
            return GoodsWindowResult;
        }
    }
}

namespace Netpower.AppBase.Common
{
    /// <summary>
    /// Options of a goods window.
    /// </summary>
    public class GoodsWindowSettings
    {
        /// <summary>
        /// Where in the program the window was opened from.
        /// </summary>
        public string PageSource { get; set; }
    }
}

namespace Netpower.Models.App
{
    /// <summary>
    /// An account user.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Whether the user has VIP rights.
        /// </summary>
        public bool IsVip { get; set; }

        /// <summary>
        /// Kind of VIP.
        /// </summary>
        public VipType VipType { get; set; }
    }

    /// <summary>
    /// Kind of VIP.
    /// </summary>
    public enum VipType
    {
        /// <summary>
        /// No VIP.
        /// </summary>
        None,
        /// <summary>
        /// Lifetime VIP.
        /// </summary>
        ShuangDan
    }

    /// <summary>
    /// Platform the program is published for.
    /// </summary>
    public enum PublishPlatform
    {
        /// <summary>
        /// Windows.
        /// </summary>
        Windows
    }
}

namespace Pay.View
{
    /// <summary>
    /// The exit retention offer view.
    /// </summary>
    public class RetainView
    {
    }
}

namespace Pay.ViewModel
{
    /// <summary>
    /// The exit retention offer view model.
    /// </summary>
    public class RetainViewModel
    {
    }
}
