/*
 * Registers the application's view models with the MvvmLight SimpleIoc container and exposes them
 * as properties for XAML bindings. Each property resolves its view model through the common
 * service locator. The class also carries one bindable frame index, which raises change
 * notification through the base view model.
 */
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
    public class ViewModelLocator : GalaSoft.MvvmLight.ViewModelBase
    {
        int frameInfoIndex=1;
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // The provider has to be set before any property getter runs, because each getter
            // reads ServiceLocator.Current, and that calls this delegate.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // A type-only registration makes SimpleIoc create each view model on its first request
            // and return that same instance for every later request without a key.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<LeftViewModel>();
            SimpleIoc.Default.Register<BottomViewModel>();
            SimpleIoc.Default.Register<CenterViewModel>();
            SimpleIoc.Default.Register<VideoCutViewModel>();
            SimpleIoc.Default.Register<GifScropViewModel>();
            SimpleIoc.Default.Register<GifTextViewModel>();
            SimpleIoc.Default.Register<GifPenViewModel>();
            SimpleIoc.Default.Register<TitleViewModel>();
            // TitleViewModel and VipInfoViewModel are registered but have no property on this
            // locator.
            SimpleIoc.Default.Register<VipInfoViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                // Resolves on every read; with the registration above, this returns the shared
                // instance rather than a new one.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
        public LeftViewModel Left
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LeftViewModel>();
            }
        }
        public BottomViewModel Bottom
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BottomViewModel>();
            }
        }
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

        public static void Cleanup()
        {
        }

        public int FrameInfoIndex
        {
            get { return frameInfoIndex; }
            // Set assigns the value and raises PropertyChanged for FrameInfoIndex only when the
            // new value differs from the current one.
            set { Set(ref frameInfoIndex, value);}
        }
    }
}
