using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace GIF.Client.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    public class ViewModelLocator:GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelLocator"/> class.
        /// </summary>
        public ViewModelLocator()
        {
            // The provider must be set before any property below resolves a view model through
            // ServiceLocator.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            
            // Each view model is registered once. SimpleIoc hands back the same instance on every
            // lookup, so the App.Locator properties share state across views.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<LeftViewModel>();
            SimpleIoc.Default.Register<BottomViewModel>();
            SimpleIoc.Default.Register<CenterViewModel>();
            SimpleIoc.Default.Register<VideoCutViewModel>();
            SimpleIoc.Default.Register<GifScropViewModel>();
            SimpleIoc.Default.Register<GifTextViewModel>();
            SimpleIoc.Default.Register<GifPenViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Gets the Left property.
        /// </summary>
        public LeftViewModel Left
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LeftViewModel>();
            }
        }

        /// <summary>
        /// Gets the Bottom property.
        /// </summary>
        public BottomViewModel Bottom
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BottomViewModel>();
            }
        }

        /// <summary>
        /// Gets the Center property.
        /// </summary>
        public CenterViewModel Center
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CenterViewModel>();
            }
        }
        public VideoCutViewModel Video
        {
            get
            {
                return ServiceLocator.Current.GetInstance<VideoCutViewModel>();
            }
        }

        public GifScropViewModel GifScrop
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GifScropViewModel>();
            }
        }

        public GifTextViewModel GifText
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GifTextViewModel>();
            }
        }

        public GifPenViewModel GifPen
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GifPenViewModel>();
            }
        }

        /// <summary>
        /// Frame index exposed for binding; it starts at 1.
        /// </summary>
        int frameInfoIndex = 1;
        public int FrameInfoIndex
        {
            get { return frameInfoIndex; }
            set { Set(ref frameInfoIndex, value); }
        }


        /// <summary>
        /// Empty; nothing is released when the locator is cleaned up.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
