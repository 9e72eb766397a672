/*
 * Login form that checks both fields are filled, sends the credentials through DataDownload and
 * handles the reply. Each field shows its warning when it loses focus while empty, and the login
 * button checks both again before starting a request. While the request runs a busy grid is shown;
 * on a successful reply the page publishes the login in Login.loginInfo, saves the credentials and
 * auto-login choice through SettingsReader, and goes back. Pressing Enter moves from the user name
 * to the password box, and from the password box submits.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using Garlalin.Connect;

namespace Garlalin
{
    public partial class LoginPage : PhoneApplicationPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        private void userNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            // Null or empty text shows the warning; any character hides it.
            if (textbox.Text != null && textbox.Text.Length > 0) {
                userNameWarnTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                userNameWarnTextBlock.Visibility = Visibility.Visible;
            }
        }
        private void passwordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordbox = sender as PasswordBox;
            if (passwordbox.Password != null && passwordbox.Password.Length > 0)
            {
                passwordWarnTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                passwordWarnTextBlock.Visibility = Visibility.Visible;
            }
        }
        private void LoginClicked(object sender, RoutedEventArgs e)
        {
            string userName = userNameTextBox.Text;
            string password = passwordBox.Password;
            // With an empty user name no request is sent, but the password warning is still
            // updated so both fields show their state at once.
            if (userName == null || userName.Length <= 0)
            {
                userNameWarnTextBlock.Visibility = Visibility.Visible;
                if (password == null || password.Length <= 0)
                {
                    passwordWarnTextBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    passwordWarnTextBlock.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // The user name is filled here, so only the password decides whether the request
                // starts.
                if (password == null || password.Length <= 0)
                {
                    passwordWarnTextBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    // A new DataDownload for each attempt, so repeated taps each get their own
                    // type and handlers.
                    DataDownload dataDownload = new DataDownload();
                    dataDownload.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted);
                    dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(dataDownload_OnDataDownloadCompleted);
                    dataDownload.Login(userName, password);
                }
            }
        }

        void dataDownload_OnDataDownloadStarted(object sender)
        {
            // Shown before the request is sent, because Start raises this event synchronously.
            loginingGrid.Visibility = Visibility.Visible;
        }

        void dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            object data = e.data;
            // Null data means a network error, which gets a different message from a rejected
            // login.
            if (data != null && data is Data.Login)
            {
                Data.Login login = data as Data.Login;
                // Only succ equal to Utils.SUCCESS_CODE (1) counts as success; any other code
                // shows the credentials message.
                if (login.succ == Utils.SUCCESS_CODE)
                {
                    Data.Login.loginInfo = login;
                    // 全局变量添加登录信息
                    Data.UserInfo userInfo = new Data.UserInfo();
                    // The boxes are read again when the reply arrives, so the saved values are
                    // what they hold at that moment.
                    userInfo.userName = userNameTextBox.Text;
                    userInfo.password = passwordBox.Password;
                    userInfo.isAutoLogin = IsAutoLoginCheckBox.IsChecked.Value;
                    SettingsReader settings = new SettingsReader();
                    // This saved UserInfo is what lets App log in automatically at the next launch
                    // when isAutoLogin is true.
                    settings.UserInfo = userInfo;

                    // With no back entry the page stays open after a successful login.
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
                else
                {
                    MessageBox.Show("用户名或密码错误");
                }
            }
            else
            {
                MessageBox.Show("网络错误，请稍后重试");
            }
            // Runs after each of the three outcomes, so the busy grid hides whenever a reply
            // arrives.
            loginingGrid.Visibility = Visibility.Collapsed;
        }

        private void textBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                //输入完成
                if (sender == userNameTextBox)
                {
                    passwordBox.Focus();
                    return;
                }
                if (sender == passwordBox)
                {
                    // Moves focus off the password box before submitting.
                    Focus();
                    // LoginClicked never reads its arguments, so passing nulls works.
                    LoginClicked(null, null);
                    return;
                }
            }
        }
    }
}
