/*
 * Shows one deal's details. On load it downloads the deal for the stored deal id, fills the buy
 * and business sections, and runs a countdown that disables buying when it ends. An introduction
 * web view slides in through a storyboard. Its HTML is loaded when that storyboard completes, or
 * when a download finishes while the view is open, and two flags track this. The back key first
 * hides that view instead of leaving the page, and the app bar buttons refresh, share by SMS and
 * open the introduction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

namespace Garlalin
{
    public partial class DealDetailPage : PhoneApplicationPage
    {
        /// <summary>
        /// True from the end of the show storyboard until the back key hides the view; both
        /// download completion and the back key read it.
        /// </summary>
        private bool hadShowBrowser = false;
        /// <summary>
        /// Set by the browser's LoadCompleted and reset on each new deal, so a newly downloaded
        /// deal's HTML is loaded again.
        /// </summary>
        private bool hadLoadedIntroduction = false;
        /// <summary>
        /// Null until the first successful download; the share and more-info buttons check it
        /// before use.
        /// </summary>
        private Data.FindDeal findDeal { get; set; }
        private SettingsReader settings = new SettingsReader();

        public DealDetailPage()
        {
            InitializeComponent();
            // The introduction HTML is only navigated to after the slide-in animation finishes or,
            // if the deal arrives later, from the download handler.
            ShowBrowserStoryboard.Completed += new EventHandler(ShowBrowserStoryboard_Completed);
            TitleWithCity titleWithCity = new TitleWithCity("今日团购");
            // The city short name is read from settings once, when the page is built.
            titleWithCity.SetCityName(settings.City.shortName);
            DealPivot.Title = titleWithCity;
            countDownControl.OnCountDownEnded += new CountDownControl.CountDownEnded(countDownControl_OnCountDownEnded);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded event, including returning to this page, so the deal is
            // downloaded again each time.
            RefreshDeal(settings.DealId);
        }

        private void ShowBrowserStoryboard_Completed(object sender, EventArgs e)
        {
            // If the deal has not arrived yet, nothing loads here; setting hadShowBrowser lets the
            // download handler load the HTML when it does.
            if (findDeal != null && !hadLoadedIntroduction)
            {
                moreInfoWebBrowser.NavigateToString(findDeal.introductionHtml);
            }
            hadShowBrowser = true;
        }

        private void countDownControl_OnCountDownEnded(object sender)
        {
            // Also called with a null sender from SetBuyContent for sold-out deals.
            BuyNowButton.IsEnabled = false;
            BuyNowButton.Content = "团购结束";
            countDownControl.Visibility = Visibility.Collapsed;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // While the introduction is open, back closes it and restores the app bar, and Cancel
            // keeps the page; otherwise back is handled normally.
            if (hadShowBrowser)
            {
                HideBrowserStoryboard.Begin();
                ApplicationBar.IsVisible = true;
                hadShowBrowser = false;
                e.Cancel = true;
            }
            base.OnBackKeyPress(e);
        }

        #region 获取团购详情

        /// <summary>
        /// Each refresh uses a new DataDownload with its own started and completed handlers.
        /// </summary>
        private void RefreshDeal(double dealId)
        {
            Connect.DataDownload dataDownload = new Connect.DataDownload();
            dataDownload.OnDataDownloadStarted += new Connect.DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted);
            dataDownload.OnDataDownloadCompleted += new Connect.DataDownload.DataDownloadCompleted(dataDownload_OnDataDownloadCompleted);
            dataDownload.FindDeal(dealId);
        }

        private void dataDownload_OnDataDownloadCompleted(object sender, Connect.DataDownloadEventArgs e)
        {
            // The spinner is hidden on success and failure alike; on failure the buy and business
            // grids stay collapsed from the started handler.
            loadingGrid.Visibility = Visibility.Collapsed;
            object data = e.data;
            if (data != null && data is Data.FindDeal)
            {
                findDeal = data as Data.FindDeal;
                SetBuyContent();
                SetBusinessContent();
                // Because the flag was just reset, the check below comes down to whether the
                // introduction view is already open.
                hadLoadedIntroduction = false;
                if (hadShowBrowser && !hadLoadedIntroduction)
                {
                    moreInfoWebBrowser.NavigateToString(findDeal.introductionHtml);
                }
            }
            else
            {
                MessageBox.Show("网络错误，请稍后重试");
            }
        }

        private void dataDownload_OnDataDownloadStarted(object sender)
        {
            loadingGrid.Visibility = Visibility.Visible;
            BuyGrid.Visibility = Visibility.Collapsed;
            BusinessGrid.Visibility = Visibility.Collapsed;
        }

        private void SetBuyContent()
        {
            middleTitleTextBlock.Text = findDeal.middleTitle;
            urlImage.Source = new BitmapImage(new Uri(findDeal.url));
            currentPriceTextBlock.Text = string.Format("￥{0}", findDeal.currentPrice);
            marketPriceTextBlock.Text = string.Format("原价:￥{0}", findDeal.marketPrice);
            // Shows market minus current price, e.g. market 100 and current 60 gives a saving of
            // 40.
            savedPriceTextBlock.Text = string.Format("节省:￥{0}", findDeal.marketPrice - findDeal.currentPrice);
            discountTextBlock.Text = string.Format("折扣:{0}折", findDeal.discount);
            saleCountTextBlock.Text = string.Format("{0}人已购买", findDeal.saleCount);
            // Sold-out deals skip the countdown and go straight to the ended state.
            if (findDeal.soldout)
            {
                countDownControl_OnCountDownEnded(null);
            }
            else
            {
                countDownControl.SetEndTime(findDeal.endDateTime);
            }
            // The grid is made visible only after every field is filled.
            BuyGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each "&lt;br/&gt;" becomes a line break, and any remaining "&lt;br&gt;" is dropped. A
        /// missing phone or address becomes empty, and a missing title shows empty; each row is
        /// hidden when empty.
        /// </summary>
        private void SetBusinessContent()
        {
            findDeal.businessPhone = (findDeal.businessPhone ?? "").Replace("<br/>", "\n");
            findDeal.businessPhone = findDeal.businessPhone.Replace("<br>", "");
            findDeal.businessAddress = (findDeal.businessAddress ?? "").Replace("<br/>", "\n");
            findDeal.businessAddress = findDeal.businessAddress.Replace("<br>", "");
            // The title is not normalized above, so its null check happens here.
            businessNameGrid.Visibility = (findDeal.businessTitle != null && (findDeal.businessTitle.Trim().Length > 0)) ? Visibility.Visible : Visibility.Collapsed;
            businessAddressGrid.Visibility = (findDeal.businessAddress != null && (findDeal.businessAddress.Trim().Length > 0)) ? Visibility.Visible : Visibility.Collapsed;
            businessTelGrid.Visibility = (findDeal.businessPhone != null && (findDeal.businessPhone.Trim().Length > 0)) ? Visibility.Visible : Visibility.Collapsed;
            businessNameTextBlock.Text = string.Format("{0}", (findDeal.businessTitle ?? "").Trim());
            // Address and phone are non-null here because of the ?? above; e.g. "A<br/>B<br>"
            // becomes "A", a line break, then "B".
            businessAddressTextBlock.Text = string.Format("{0}", findDeal.businessAddress.Trim());
            businessTelTextBlock.Text = string.Format("{0}", findDeal.businessPhone.Trim());
            BusinessGrid.Visibility = Visibility.Visible;
        }

        private void BuyNowButton_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            // The buy-now URL comes from the API helper for this deal's id and is encoded before
            // the external browser opens it.
            webBrowserTask.URL = UrlEncode.UrlEncodeUnicode(Connect.HttpAPIUrls.GetDealBuyNowUri(findDeal.id));
            webBrowserTask.Show();
        }

        #endregion

        private void RefreshIconButton_Click(object sender, EventArgs e)
        {
            // Reloads by settings.DealId, not by the id of the deal now shown.
            RefreshDeal(settings.DealId);
        }

        private void ShareIconButton_Click(object sender, EventArgs e)
        {
            if (findDeal != null)
            {
                // The link combines the city's areaId from settings with the deal id.
                string body = "乐享团购:" + findDeal.middleTitle + " 去看看吧: http://m.groupbuy.example/?areaId=" + settings.City.areaId + "&id=" + findDeal.id;
                SmsComposeTask smsComposeTask = new SmsComposeTask();
                smsComposeTask.Body = body;
                smsComposeTask.Show();
            }
        }

        private void moreInfoWebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Stops the storyboard's completion handler from navigating to the same HTML again.
            hadLoadedIntroduction = true;
            // The browser replaces the progress bar only once its HTML has loaded.
            moreInfoWebBrowser.Visibility = Visibility.Visible;
            moreInfoProgressBar.Visibility = Visibility.Collapsed;
        }

        private void MoreInfoIconButton_Click(object sender, EventArgs e)
        {
            if (findDeal != null)
            {
                // The app bar stays hidden while the view is open, and the back key restores it.
                ApplicationBar.IsVisible = false;
                ShowBrowserStoryboard.Begin();
            }
        }
    }
}
