/*
 * Application root that owns the phone frame and keeps the shared login alive through the app
 * lifecycle. On launch, if no login is held in memory and stored credentials have auto-login set,
 * it starts a background login through DataDownload and stores the parsed reply in the static
 * Login.loginInfo; it also opens a game-service session if none exists. Deactivation saves
 * loginInfo through SettingsReader and activation restores it, and closing shuts the session. The
 * frame is created in the constructor but becomes the RootVisual only after its first navigation.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Garlalin.Connect;
using Garlalin.Data;

namespace Garlalin
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Guards InitializePhoneApplication so a second call neither creates another frame nor
        /// attaches its handlers twice.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Settings wrapper; this class uses it for the saved UserInfo and for the LastLogin
        /// snapshot.
        /// </summary>
        private SettingsReader settings = new SettingsReader();
        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {//全局未捕获的异常的处理事件，默认情况下只能捕获UI线程异常
            UnhandledException += Application_UnhandledException;

            // 显示图形分析信息，
            // 由于在显示图形分析信息的过程中不会释放 GPU 内存，因此不能藉此检查应用程序中的内存使用量。
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();
            InitializePhoneApplication();
        }


        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Skips auto-login when a login is already held in memory.
            if (Data.Login.loginInfo == null)
            {
                UserInfo userInfo = settings.UserInfo;
                // A null UserInfo means no saved credentials, which is also the state after logout
                // on MyGarlalinPage.
                if (userInfo != null && userInfo.isAutoLogin)
                {
                    // The reply arrives later on the completion event; launching does not wait for
                    // it.
                    DataDownload dataDownload = new DataDownload();
                    dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(loginDataDownload_OnDataDownloadCompleted);
                    dataDownload.Login(userInfo.userName, userInfo.password);
                }
            }
            // Opens the session only when none exists; Application_Closing closes it again.
            if (OpenXLive.XLiveGameManager.CurrentSession == null)
            {
                OpenXLive.Features.GameSession session = OpenXLive.XLiveGameManager.CreateSession("YOUR_OPENXLIVE_SECRET_KEY");
                session.CreateSessionCompleted += new OpenXLive.Features.AsyncEventHandler(session_CreateSessionCompleted);
                session.Open();
            }
        }

        void session_CreateSessionCompleted(object sender, OpenXLive.AsyncEventArgs e)
        {
        }
        // 自动加载登录
        void loginDataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            object data = e.data;
            // A null result from a failed request leaves loginInfo unchanged, so pages keep
            // showing the logged-out state.
            if (data != null && data is Data.Login)
            {
                Data.Login.loginInfo = data as Data.Login;
            }
        }


        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Pairs with Application_Deactivated: the snapshot saved there replaces whatever the
            // static field holds now.
            Data.Login.loginInfo = settings.LastLogin;

            OpenXLive.XLiveGameManager.Activated();
        }


        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Saves the current login, possibly null, so it can be restored on activation.
            settings.LastLogin = Data.Login.loginInfo;

            OpenXLive.XLiveGameManager.Deactivated();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            //一般在程序退出时释放游戏的会话，
            if (OpenXLive.XLiveGameManager.CurrentSession != null)
            {
                //释放游戏的会话
                OpenXLive.XLiveGameManager.CurrentSession.Close();
            }
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Only breaks into an attached debugger; nothing else is done about the failed
            // navigation.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is left unset here, so the exception is not marked handled.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }


        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // 创建框架但先不要将它设置为 RootVisual；这使得启动屏幕保持活动状态。
            RootFrame = new PhoneApplicationFrame();
            // The handler sets the RootVisual on the first completed navigation, so the splash
            // screen stays up until a page is ready.
            RootFrame.Navigated += new NavigatedEventHandler(CompleteInitializePhoneApplication);

            // 处理导航失败
            RootFrame.NavigationFailed += new NavigationFailedEventHandler(RootFrame_NavigationFailed);
            phoneApplicationInitialized = true;

        }
        /// <summary>
        /// Runs once, on the frame's first Navigated event, and then detaches itself.
        /// </summary>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 将 RootVisual 设置为可让应用程序呈现的 PhoneApplicationFrame。
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 删除此处理程序，因为不再需要它
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
