/*
 * Starts the WPF application and shows its main window. Exception handlers for the UI thread,
 * tasks and the app domain are attached first, so faults in the later startup steps reach them.
 * Language resources are then loaded and the FFME media library is pointed at FFmpeg binaries in
 * the application folder. The libraries are loaded once synchronously and again in the background;
 * if the background load fails, an error is shown and the app shuts down. Three GIF working
 * folders are cleared before the main window is created.
 */
using Common.Core;
using GIF.Client.Utility;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;

namespace GIF.Client
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A single shared instance, created when App is first used and reachable from anywhere
        /// through this static field.
        /// </summary>
        public static readonly WindowStatus PreviousWindowStatus = new WindowStatus();

        /// <summary>
        /// Gets the locator.
        /// </summary>
        /// <value>The locator.</value>
        public static ViewModel.ViewModelLocator Locator
        {
            get
            {
                // Reads the ViewModelLocator declared in the application resources under the key
                // Locator; the as cast yields null if that entry is missing or of another type.
                return Current.Resources["Locator"] as ViewModel.ViewModelLocator;
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            LanguageHelper.LoadLanguage(Application.Current.Resources.MergedDictionaries);

            // Path.Combine with a single element returns it unchanged, so FFmpeg is expected
            // directly in the application's base directory.
            Unosquare.FFME.Library.FFmpegDirectory = Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory });
            Unosquare.FFME.Library.FFmpegLoadModeFlags = FFmpeg.AutoGen.FFmpegLoadMode.FullFeatures;
            // ON X86 it's slower to execute. However, on x64 it is noticeably faster
            Unosquare.FFME.Library.EnableWpfMultiThreadedVideo = !Debugger.IsAttached;
            // In any case, make sure we load FFmpeg libraries before we create any instance of a media element
            Unosquare.FFME.Library.LoadFFmpeg();
            // Perform then an asynchronous refresh.
            Task.Run(async () =>
            {
                try
                {
                    // Runs after the synchronous load above; an exception here is caught below
                    // rather than being lost inside the task.
                    await Unosquare.FFME.Library.LoadFFmpegAsync();
                }
                catch (Exception ex)
                {
                    // This runs on a thread-pool thread, so the message box is marshalled to the
                    // UI dispatcher; the null checks cover an application that is already shutting
                    // down.
                    Dispatcher dispatcher = Application.Current?.Dispatcher;
                    if (dispatcher != null)
                    {
                        await dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(this.MainWindow,
                                $"Unable to Load FFmpeg Libraries from path:\r\n" +
                                        $"    {Unosquare.FFME.Library.FFmpegDirectory}\r\n" +
                                        $"Make sure the above folder contains FFmpeg shared binaries (dll files) for the applicantion's architecture ({(Environment.Is64BitProcess ? "64-bit" : "32-bit")})\r\n" +
                                        $"TIP: You can download builds from https://ffmpeg.zeranoe.com/builds/\r\n{ex.GetType().Name}: {ex.Message}\r\n\r\nApplication will exit.",
                                "FFmpeg Error", MessageBoxButton.OK, MessageBoxImage.Error);

                            // Exits once the user dismisses the error, because the media element
                            // depends on these libraries.
                            Application.Current?.Shutdown();
                        }));
                    }
                }
            });

            // Runs before the main window exists, so working folders left by an earlier run are
            // removed before the window is shown.
            StartUp();

            MainWindow main = new MainWindow();
            main.Show();
            Application.Current.MainWindow = main;
        }
        private void StartUp()
        {
            // Each folder is deleted recursively with its contents. One try covers all three
            // deletes, so a failure such as a locked file is swallowed and the folders after it
            // are left in place.
            try
            {
                if (Directory.Exists(GifHelper.EncoderImagePath))
                {
                    Directory.Delete(GifHelper.EncoderImagePath, true);
                }
                if (Directory.Exists(GifHelper.VideoPath))
                {
                    Directory.Delete(GifHelper.VideoPath, true);
                }
                if (Directory.Exists(GifHelper.ReduceImagePath))
                {
                    Directory.Delete(GifHelper.ReduceImagePath, true);
                }
            }
            catch (Exception)
            {
            }
        }
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }
        public void TaskbarIconInit()
        {
        }
        /// <summary>
        /// 当应用程序域中发生未处理的异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                StringBuilder strDebugInfo = new StringBuilder();
                // IsTerminating is true when the runtime will end the process after this handler
                // returns, so a fatal notice is put first.
                if (e.IsTerminating)
                {
                    strDebugInfo.Append("程序发生致命错误，将终止，请联系运营商！\n");
                }

                strDebugInfo.Append("捕获未处理异常：");
                // ExceptionObject is typed as object because a thrown value need not derive from
                // Exception; in that case its text is appended directly.
                if (e.ExceptionObject is Exception exception)
                {
                    strDebugInfo.Append(exception.Message + exception.StackTrace);
                }
                else
                {
                    strDebugInfo.Append(e.ExceptionObject);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 当一个线程内 发生未处理的异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                string strDebugInfo = "捕获线程内未处理异常：" + e.Exception.Message;

                //属于未订阅异常
                e.SetObserved();
            }
            catch
            {
            }
        }
        /// <summary>
        /// 当UI线程中发生未处理的异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                //成功应对异常状态
                e.Handled = true;
            }
            catch
            {
            }
        }
    }
}
