/*
 * About page whose tap handlers each hand off to a phone launcher: one opens the email composer
 * with a fixed recipient, and two open the web browser at fixed addresses. No state is kept; each
 * handler builds a fresh task object and calls Show, which leaves the app for the system task.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Microsoft.Phone.Tasks;

namespace Garlalin
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        private void sendEmailClicked(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "OpenXLive@gmail.com";
            emailComposeTask.Show();
        }

        /// <summary>
        /// Takes mouse-button event args, so it runs when the pointer is released rather than on a
        /// Click event.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask wbt = new WebBrowserTask();
            wbt.URL = "http://www.openxlive.net";
            wbt.Show();
        }

        private void mGarlalinClicked(object sender, RoutedEventArgs e)
        {
            WebBrowserTask wbt = new WebBrowserTask();
            wbt.URL = "http://m.dealsite.example";
            wbt.Show();
        }
    }
}
