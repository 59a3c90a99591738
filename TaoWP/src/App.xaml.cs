/*
 * Starts the phone application. The constructor hooks a global exception handler, loads the XAML
 * resources, then builds the root navigation frame. The frame is created once, guarded by a flag.
 * It becomes the visible root only after its first navigation, when the one-shot Navigated handler
 * assigns it and then detaches itself. Failed navigations and unhandled exceptions only break into
 * an attached debugger.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace TaoWP
{
    public partial class App : Application
    {
        // 提供对电话应用程序的根框架的轻松访问。
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {
            // 全局异常处理程序。
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 电话特定的初始化
            InitializePhoneApplication();

            // 调试模式（不在生产中）下有用的展示帮助图形。
            if (Debugger.IsAttached)
            {
                // 显示当前帧速率计数器
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // 禁用应用程序空闲检测
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }

        // 应用程序启动时执行的代码。
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 应用程序返回前台时执行的代码。
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // 应用程序转入后台时执行的代码。
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 在应用程序关闭时执行的代码。
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航失败时执行的代码。
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 导航过程失败；中断到调试器。
                System.Diagnostics.Debugger.Break();
            }
        }

        // 未处理异常代码。
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is not marked handled here, so without a debugger it stays unhandled.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 未处理的异常；调试器中断。
                System.Diagnostics.Debugger.Break();
            }
        }

        #region 电话应用程序初始化

        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            // The guard keeps a second call from replacing RootFrame and subscribing the handlers
            // again.
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion
    }
}
