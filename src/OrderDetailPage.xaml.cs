/*
 * Shows one order's details, fetched for the order id in settings, and recovers from an expired
 * login by logging in again with the stored credentials and refetching. Refresh starts a
 * DataDownload whose started handler shows a loading grid and whose completed handler either fills
 * the text blocks or, on a non-success code, offers to log in. The login completion replaces the
 * shared static Login.loginInfo and calls Refresh again on success. TreeHelpers adds extension
 * methods that walk the visual tree upward from an element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Garlalin.Data;
using Garlalin.Connect;

namespace Garlalin
{
    internal static class TreeHelpers
    {
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            // The walk stops at the first parent that is not a FrameworkElement, because the as
            // cast yields null there, even if higher ancestors exist.
            var parent = node.GetVisualParent();
            while (parent != null)
            {
                yield return parent;
                parent = parent.GetVisualParent();
            }
        }

        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }

    public partial class OrderDetailPage : PhoneApplicationPage
    {
        private SettingsReader settings = new SettingsReader();
        public OrderDetailPage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            // With no login info nothing is requested, and the page keeps whatever it already
            // shows.
            if (Garlalin.Data.Login.loginInfo != null)
            {
                // A fresh DataDownload is built on each call with its own handlers, so repeated
                // refreshes do not stack handlers on one object.
                DataDownload task = new DataDownload();
                task.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted);
                task.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(dataDownload_OnDataDownloadCompleted);
                task.FindOrder(Garlalin.Data.Login.loginInfo.userId, Garlalin.Data.Login.loginInfo.ticket, settings.OrderId);
            }
        }

        private void dataDownload_OnDataDownloadStarted(object sender)
        {
            loadingGrid.Visibility = Visibility.Visible;
            ContentPanel.Visibility = Visibility.Collapsed;
        }

        private void dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            loadingGrid.Visibility = Visibility.Collapsed;
            var r = e.data;
            if (r != null && r is Garlalin.Data.FindOrder)
            {
                var response = r as Garlalin.Data.FindOrder;
                // Any code other than SUCCESS_CODE is treated as an expired login, not as a
                // missing order.
                if (response.succ == Utils.SUCCESS_CODE)
                {
                    titleTextBlock.Text = response.item.title;
                    numberTextBlock.Text = String.Format("{0}", response.item.count);
                    priceTextBlock.Text = String.Format("￥{0}", response.item.money);
                    buyTimeTextBlock.Text = response.item.timeString;
                    statusTextBlock.Text = response.item.status;
                    addressTextBlock.Text = response.item.deliver_address;
                }
                else
                {
                    MessageBoxResult relaunch = MessageBox.Show("登录信息已过期，是否重新登录？", "", MessageBoxButton.OKCancel);
                    if (relaunch == MessageBoxResult.OK)
                    {
                        DataDownload task = new DataDownload();
                        task.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(loginDataDownload_OnDataDownloadStarted);
                        task.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(loginDataDownload_OnDataDownloadCompleted);
                        task.Login(settings.UserInfo.userName, settings.UserInfo.password);
                    }
                }
            }
            else
            {
                MessageBox.Show("网络错误，请稍后重试");
            }
            // Runs on every outcome, so the content panel reappears even after an error, showing
            // whatever text it held before.
            ContentPanel.Visibility = Visibility.Visible;
        }

        private void loginDataDownload_OnDataDownloadStarted(object sender)
        {
            loginingGrid.Visibility = Visibility.Visible;
        }

        private void loginDataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            loginingGrid.Visibility = Visibility.Collapsed;
            var r = e.data;
            if (r != null && r is Garlalin.Data.Login)
            {
                // loginInfo is replaced before the code is checked, so a failed login leaves a
                // non-null loginInfo and later Refresh calls still send a request.
                Garlalin.Data.Login.loginInfo = r as Garlalin.Data.Login;
                if (Garlalin.Data.Login.loginInfo.succ == Utils.SUCCESS_CODE)
                {
                    // Refetching with the new ticket closes the loop; if the server rejects the
                    // order request again, the user is asked again.
                    Refresh();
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
        }
    }
}
