/*
 * Account page that switches between a logged-out and a logged-in view according to the static
 * Login.loginInfo. SetLogState runs on each load and after logout; with a login it fills the name,
 * balance and savings texts and enables the coupons and orders buttons, and without one it hides
 * those details and offers the login button. Logout clears both the in-memory login and the saved
 * UserInfo, so App will not log in automatically at the next launch. Other handlers navigate to
 * the login, coupons and orders pages, or dial the number shown on the tapped button.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

using Garlalin.Data;

namespace Garlalin
{
    public partial class MyGarlalinPage : PhoneApplicationPage
    {

        private SettingsReader settings = new SettingsReader();

        public MyGarlalinPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Loaded runs again when the page is returned to, so a login made on LoginPage shows up
        /// here.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            SetLogState();
        }

        private void ServerCall(object sender, RoutedEventArgs e)
        {
            PhoneCallTask phoneCallTask =
            new PhoneCallTask();
            phoneCallTask.DisplayName = "团购网客服电话";
            // The dialed number is the button's own text, so what is displayed and what is dialed
            // are the same string.
            phoneCallTask.PhoneNumber = (sender as Button).Content as string;
            phoneCallTask.Show();
        }

        private void loginButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
        }

        private void couponsButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CouponsPivotPage.xaml", UriKind.Relative));
        }

        private void ordersButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/OrdersPivotPage.xaml", UriKind.Relative));
        }

        private void logoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the saved UserInfo as well stops App from logging in automatically at the
            // next launch.
            Data.Login.loginInfo = null;
            settings.UserInfo = null;
            SetLogState();
        }

        private void SetLogState()
        {
            Data.Login login = Data.Login.loginInfo;
            if (login == null)
            {
                unlogUserInfoGrid.Visibility = Visibility.Visible;
                logedUserInfoPanel.Visibility = Visibility.Collapsed;

                couponsButton.IsEnabled = false;
                ordersButton.IsEnabled = false;

                loginButton.Visibility = Visibility.Visible;
                logoutButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                unlogUserInfoGrid.Visibility = Visibility.Collapsed;
                logedUserInfoPanel.Visibility = Visibility.Visible;

                // 取出数据
                userNameTextBlock.Text = string.Format("{0}", login.name);
                // balance and moneySave are doubles in default formatting plus a suffix, so 12.5
                // becomes "12.5 元".
                balanceTextBlock.Text = string.Format("{0} 元", login.balance);
                moneySaveTextBlock.Text = string.Format("{0} 元", login.moneySave);
                // The user name shown here comes from the saved UserInfo, not from the login
                // reply.
                logedUserNameTextBlock.Text = settings.UserInfo.userName;

                couponsButton.IsEnabled = true;
                ordersButton.IsEnabled = true;

                loginButton.Visibility = Visibility.Collapsed;
                logoutButton.Visibility = Visibility.Visible;
            }
            // The content panel is revealed only after the view has been set, whichever branch
            // ran.
            ContentPanel.Visibility = Visibility.Visible;
        }

        private void activeHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
