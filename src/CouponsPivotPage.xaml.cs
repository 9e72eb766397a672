/*
 * Shows the user's coupons in a Pivot with three tabs, ordered by buy time, by expire time, or
 * already used, and loads them page by page. The Pivot's selected index is cast to
 * CouponOrderByState, and the same number indexes the three-element arrays that hold each tab's
 * state. The first visit to a tab, and each drag that ends at the bottom of its list, calls
 * Refresh. Refresh requests the tab's next page, and DownloadCompleted appends that page to the
 * shared couponCollection resource. If the server does not answer with success, the user can log
 * in again with the stored credentials, and the current tab is then reloaded. The app bar button
 * clears the current tab and starts it again from page 0.
 */
using Microsoft.Phone.Controls;
using Garlalin.Connect;
using Garlalin.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CouponOrderByState = Garlalin.Data.FindCoupons.CouponOrderByState;

namespace Garlalin
{
    public partial class CouponsPivotPage : PhoneApplicationPage
    {
        /// <summary>
        /// The next page number to request for each tab. It starts at 0, goes up by one after each
        /// successful page, and is set back to 0 by the app bar button.
        /// </summary>
        int[] couponsCurPage = new int[3]; 
        /// <summary>
        /// Set after a tab's first successful page, so that going back to that tab does not
        /// download it again.
        /// </summary>
        bool[] hadLoadedItem = new bool[3]; 
        /// <summary>
        /// The ScrollViewer inside each tab's list box. It is filled in LoadedPivotItem before that
        /// tab's first download, and DownloadNewCoupons reads it without a null check.
        /// </summary>
        ScrollViewer[] listboxScrollviewer = new ScrollViewer[3]; 
        /// <summary>
        /// The total coupon count the server last reported for each tab. It stays 0 until the first
        /// page arrives, so no further pages are asked for before then.
        /// </summary>
        int[] couponsCount = new int[3]; 
        /// <summary>
        /// Supplies the stored user name and password for logging in again, and carries the tapped
        /// coupon to the detail page.
        /// </summary>
        private SettingsReader settings = new SettingsReader(); 
        /// <summary>
        /// True from Refresh until DownloadCompleted for the same tab, so that a scroll, tab change
        /// or button press cannot start a second request for the same page.
        /// </summary>
        private bool[] isDownloading = new bool[3]; 

        public CouponsPivotPage()
        {
            InitializeComponent();
        }

        private void CouponsPivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // The index must be 0, 1 or 2, in the same order as the enum values, because it is
            // used both as an array index and as a CouponOrderByState.
            int page_index = CouponsPivot.SelectedIndex;
            // A tab downloads its first page only once, and not again while it is downloading; later
            // visits keep the list already built.
            if (!hadLoadedItem[page_index] && !isDownloading[page_index])
            {
                // The ScrollViewer is looked up once and cached, because DownloadNewCoupons reads
                // its offsets on every manipulation.
                if (listboxScrollviewer[page_index] == null)
                    listboxScrollviewer[page_index] = Utils.FindChildOfType<ScrollViewer>(GetListBox((CouponOrderByState)page_index));

                // On a first visit couponsCurPage is still 0, so the first page is requested.
                Refresh((CouponOrderByState)page_index);
            }
        }

        /// <summary>
        /// All three tabs share this handler. DownloadCompleted hides the overlay again.
        /// </summary>
        void dataDownload_OnDataDownloadStarted(object sender)
        {
            loadingGrid.Visibility = Visibility.Visible;
        }

        #region DownloadCompleted
        /// <summary>
        /// Each tab has its own completion handler so that DownloadCompleted knows which tab the
        /// data belongs to, because the event args carry only the data.
        /// </summary>
        private void buyTime_dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            DownloadCompleted(CouponOrderByState.BuyTime, e.data);
        }

        private void expireTime_dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            DownloadCompleted(CouponOrderByState.ExpireTime, e.data);
        }

        private void hadUsed_dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            DownloadCompleted(CouponOrderByState.HadUsed, e.data);
        }

        /// <summary>
        /// Runs when a drag on the list ends, and lets DownloadNewCoupons decide whether the list
        /// has been scrolled to its end.
        /// </summary>
        private void buyTimeListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DownloadNewCoupons(CouponOrderByState.BuyTime);
        }

        private void expireTimeListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DownloadNewCoupons(CouponOrderByState.ExpireTime);
        }

        private void hadUsedListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DownloadNewCoupons(CouponOrderByState.HadUsed);
        }

        private void DownloadNewCoupons(CouponOrderByState coupon_index)
        {
            // A further page is requested only when all four checks pass. The list must not be
            // empty, the vertical offset plus a tolerance must pass the scrollable height, the
            // server total must be larger than the shown count, and no download may be running.
            // For example, with a total of 25 and 20 items shown at the bottom, page
            // couponsCurPage is fetched. With a total of 20 and 20 items shown, nothing happens.
            int page_index = (int)coupon_index;
            //开始下载更多单子
            if (GetListBox(coupon_index).Items.Count > 0
                && listboxScrollviewer[page_index].VerticalOffset + Utils.LISTBOX_V_OFFSET_MISTAKE > listboxScrollviewer[page_index].ScrollableHeight
                && couponsCount[page_index] > GetListBox(coupon_index).Items.Count
                && !isDownloading[page_index]
                )
            {//还有下一页                
                Refresh(coupon_index);
            }
        }

        /// <summary>
        /// Does nothing when Login.loginInfo is null. Otherwise it creates a new DataDownload for
        /// each call and wires the shared start handler and this tab's completion handler. It then
        /// asks for page couponsCurPage of the tab, using the login's userId and ticket.
        /// </summary>
        private void Refresh(CouponOrderByState coupon_index)
        {
            if (Login.loginInfo != null)
            {
                GetEmptyGrid(coupon_index).Visibility = Visibility.Collapsed; //下载新的单子时，没有单子提示框先隐藏
                DataDownload dataDownload = new DataDownload(); //声明一个数据下载类

                dataDownload.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted); //传入数据下载开始方法
                switch (coupon_index)
                {
                    case CouponOrderByState.BuyTime:
                        dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(buyTime_dataDownload_OnDataDownloadCompleted); //传入数据下载完成方法
                        break;
                    case CouponOrderByState.ExpireTime:
                        dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(expireTime_dataDownload_OnDataDownloadCompleted); //传入数据下载完成方法
                        break;
                    case CouponOrderByState.HadUsed:
                        dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(hadUsed_dataDownload_OnDataDownloadCompleted); //传入数据下载完成方法
                        break;
                }

                // The flag is set before the request is sent, so any event that arrives while the
                // request is running is ignored.
                isDownloading[(int)coupon_index] = true;
                dataDownload.FindCoupons(Login.loginInfo.userId, Login.loginInfo.ticket, couponsCurPage[(int)coupon_index], coupon_index); //下载订单
            }
        }

        /// <summary>
        /// Handles three outcomes: a successful page, a non-success code that offers a new login,
        /// and missing or wrong-typed data that shows a network error. The downloading flag is
        /// cleared in every case.
        /// </summary>
        private void DownloadCompleted(CouponOrderByState coupon_index, Object data)
        {
            int page_index = (int)coupon_index;
            loadingGrid.Visibility = Visibility.Collapsed; //下载完成，载入框隐藏

            if (data != null && data is FindCoupons)
            {
                FindCoupons findCoupons = data as FindCoupons;
                // Any succ value other than Utils.SUCCESS_CODE is treated as an expired login.
                if (findCoupons.succ == Utils.SUCCESS_CODE)
                {
                    // The total from the server is kept to decide in DownloadNewCoupons whether
                    // more pages remain.
                    couponsCount[page_index] = findCoupons.count;
                    switch (coupon_index)
                    {
                        case CouponOrderByState.BuyTime:
                            (Resources["couponCollection"] as Coupons).AddBuyTimeCouponsCollection(findCoupons); //订单集合添加单子
                            break;
                        case CouponOrderByState.ExpireTime:
                            (Resources["couponCollection"] as Coupons).AddExpireTimeCouponsCollection(findCoupons); //订单集合添加单子
                            break;
                        case CouponOrderByState.HadUsed:
                            (Resources["couponCollection"] as Coupons).AddHadUsedCouponsCollection(findCoupons); //订单集合添加单子
                            break;
                    }

                    // The page number moves on only after a success, so a failed request asks for
                    // the same page again next time.
                    couponsCurPage[page_index]++;// 当前页码加一
                    // Whether to show the empty hint is decided from the list box's item count
                    // after the page has been appended.
                    GetEmptyGrid(coupon_index).Visibility = GetListBox(coupon_index).Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed; //判断是否显示没有订单文本框
                    hadLoadedItem[page_index] = true;                    
                }
                else if (MessageBox.Show("登录信息已过期，是否重新登录？", "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {//失效，重新登录
                    // Only when the user presses OK. This starts a new login with the stored user
                    // name and password, and loginDataDownload_OnDataDownloadCompleted carries on
                    // from there.
                    DataDownload dataDownload = new DataDownload(); //声明一个数据下载类
                    dataDownload.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(loginDataDownload_OnDataDownloadStarted); //传入数据下载开始方法
                    dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(loginDataDownload_OnDataDownloadCompleted); //传入数据下载完成方法
                    dataDownload.Login(settings.UserInfo.userName, settings.UserInfo.password); //传入登录信息，尝试登录
                }
            }
            else
            {
                MessageBox.Show("网络错误，请稍后重试");
            }

            // Cleared whatever the outcome, so a later scroll, tab visit or button press can try
            // again.
            isDownloading[page_index] = false;
        }

        private void loginDataDownload_OnDataDownloadStarted(object sender)
        {
            loginingGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The returned Login replaces Login.loginInfo before succ is checked. On success, the tab
        /// that is selected now is refreshed, and it may not be the tab whose request failed.
        /// </summary>
        private void loginDataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            loginingGrid.Visibility = Visibility.Collapsed;
            var data = e.data;

            if (data != null && data is Login)
            {
                Login.loginInfo = data as Login;
                if (Login.loginInfo.succ == Utils.SUCCESS_CODE)
                { //登录成功                        
                    // Its couponsCurPage was not advanced by the failed request, so the same page
                    // is requested again.
                    Refresh((CouponOrderByState)CouponsPivot.SelectedIndex);
                }
                else
                    MessageBox.Show("用户名或密码错误");
            }
            else
                MessageBox.Show("网络错误，请稍后重试");
        }
        #endregion

        /// <summary>
        /// Maps a tab's enum value to its list box. Any other value gives null.
        /// </summary>
        private ListBox GetListBox(CouponOrderByState coupon_index)
        {
            switch (coupon_index)
            {
                case CouponOrderByState.BuyTime:
                    return buyTimeListBox;
                case CouponOrderByState.ExpireTime:
                    return expireTimeListBox;
                case CouponOrderByState.HadUsed:
                    return hadUsedListBox;
                default: return null;
            }
        }

        /// <summary>
        /// Maps a tab's enum value to the grid shown when that tab has no coupons. Any other value
        /// gives null.
        /// </summary>
        private Grid GetEmptyGrid(CouponOrderByState coupon_index)
        {
            switch (coupon_index)
            {
                case CouponOrderByState.BuyTime:
                    return buyTimeEmptyGrid;
                case CouponOrderByState.ExpireTime:
                    return expireTimeEmptyGrid;
                case CouponOrderByState.HadUsed:
                    return hadUsedEmptyGrid;
                default: return null;
            }
        }

        /// <summary>
        /// Ignored while the current tab is downloading. Otherwise it empties that tab's part of
        /// the shared collection and resets its page to 0, so the download starts again from the
        /// first page. couponsCount keeps its old value until the new page arrives.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            int page_index = CouponsPivot.SelectedIndex; //获取当前Pivot的页码
            if (!isDownloading[page_index])
            {
                switch ((CouponOrderByState)page_index)
                {
                    case CouponOrderByState.BuyTime:
                        (Resources["couponCollection"] as Coupons).ClearBuyTimeCoupons(); //订单缓存回收
                        break;
                    case CouponOrderByState.ExpireTime:
                        (Resources["couponCollection"] as Coupons).ClearExpireTimeCoupons(); //订单缓存回收
                        break;
                    case CouponOrderByState.HadUsed:
                        (Resources["couponCollection"] as Coupons).ClearHadUsedCoupons(); //订单缓存回收
                        break;
                }
                couponsCurPage[page_index] = 0;
                Refresh((CouponOrderByState)page_index); //重新下载订单
            }
        }

        /// <summary>
        /// When a coupon is tapped, it is stored through settings, which also saves it to isolated
        /// storage, and the detail page is opened.
        /// </summary>
        private void couponListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            var selectedItem = listBox.SelectedItem;
            if (selectedItem is Coupon)
            {
                settings.Coupon = selectedItem as Coupon;
                NavigationService.Navigate(new Uri("/CouponDetailPage.xaml", UriKind.Relative));
            }

            // The handler is detached while the selection is reset to -1, because that reset
            // raises SelectionChanged again. Clearing the selection lets the same coupon be tapped
            // again later.
            listBox.SelectionChanged -= couponListBoxSelectionChanged;
            listBox.SelectedIndex = -1;
            listBox.SelectionChanged += couponListBoxSelectionChanged;
        }
    }
}
