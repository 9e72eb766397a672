/*
 * Shows the coupon stored in settings.Coupon and offers actions to open its deal and to share its
 * code by text message. The coupon is read once in the constructor, and the controls are filled
 * when the page loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;

namespace Garlalin
{
    public partial class CouponDetailPage : PhoneApplicationPage
    {
        SettingsReader settings = new SettingsReader();
        Data.Coupon coupon;

        public CouponDetailPage()
        {
            InitializeComponent();
            coupon = settings.Coupon;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            passwordTextBlock.Text = coupon.passwordString;
            titleTextBlock.Text = coupon.title;
            urlImage.Source = new BitmapImage(new Uri(coupon.dealImage));
            string tempStr = coupon.busInfo;
            // The business-info and phone rows are collapsed when their text is null or empty.
            busInfoGrid.Visibility = (tempStr!=null&&tempStr.Length>0)?Visibility.Visible:Visibility.Collapsed;
            busInfoTextBox.Text = tempStr;
            tempStr = coupon.mobile;
            mobileGrid.Visibility = (tempStr != null && tempStr.Length > 0) ? Visibility.Visible : Visibility.Collapsed;
            mobileTextBlock.Text = tempStr;
            ContentPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void DetailClicked(object sender, RoutedEventArgs e)
        {
            // Passes the deal id through settings, as MainPage does, before opening the deal page.
            settings.DealId = coupon.dealId;
            NavigationService.Navigate(new Uri("/DealDetailPage.xaml", UriKind.Relative));
        }

        private void shareIconButtonClicked(object sender, EventArgs e)
        {
            if (coupon != null)
            {
                // The message carries the title and the coupon code, and adds the merchant phone
                // only when one is set.
                string bodyStr = "团购网:感谢团购"+coupon.title+"，消费码为"+coupon.password+(string.IsNullOrEmpty(coupon.mobile)?"":"，商家电话:"+coupon.mobile)+"。[OPI]";
                SmsComposeTask smsComposeTask = new SmsComposeTask();  
                smsComposeTask.Body = bodyStr;  
                smsComposeTask.Show(); 
            }
        }
    }
}
