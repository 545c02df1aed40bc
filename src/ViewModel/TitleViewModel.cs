using GalaSoft.MvvmLight;

namespace GIF.Client.ViewModel
{
    /// <summary>
    /// View model registered for the title bar.
    /// </summary>
    public class TitleViewModel : ViewModelBase
    {
    }
}
