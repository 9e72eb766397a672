/*
 * Shows the user's orders in three pivot tabs: all, unpaid and paid. Each tab has its own list
 * box, next page number, server total, loaded flag and in-flight flag, kept in parallel arrays
 * indexed by OrderIndex. A tab's first page loads when it is first shown, and scrolling near the
 * bottom fetches the next page while fewer items are listed than the server's total. Each response
 * goes through a per-tab handler into DownloadCompleted, which appends it to the shared
 * "orderCollection" resource and advances that tab's page. If the server reports failure, the page
 * offers to log in again with stored credentials and then reloads the selected tab.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace Garlalin
{
    public partial class OrdersPivotPage : PhoneApplicationPage
    {
        /// <summary>
        /// Values equal the pivot's SelectedIndex for each tab and index the parallel arrays and
        /// Data.FindOrders.STATUS_CODE.
        /// </summary>
        enum OrderIndex
        {
            ALL_INDEX = 0,
            NOPAY_INDEX = 1,
            PAYED_INDEX = 2
        }

        /// <summary>
        /// Next page to request per tab: starts at 0, goes up by one after each successful page and
        /// returns to 0 when the refresh button is used.
        /// </summary>
        private int[] ordersCurPage = new int[3];
        private bool[] hadLoadedItem = new bool[3];
        /// <summary>
        /// Each list box's inner ScrollViewer, looked up the first time its tab loads and reused by
        /// DownloadNewOrders.
        /// </summary>
        private ScrollViewer[] listboxScrollviewer = new ScrollViewer[3];
        /// <summary>
        /// Server-reported total per tab; paging stops once the list box holds that many items.
        /// </summary>
        private int[] ordersCount = new int[3];
        /// <summary>
        /// Set just before a request and cleared at the end of DownloadCompleted, so scroll, tab
        /// and refresh triggers never start a second request for the same tab.
        /// </summary>
        private bool[] isDownloading = new bool[3];
        private SettingsReader settings = new SettingsReader();

        public OrdersPivotPage()
        {
            InitializeComponent();
        }

        private void Pivot_LoadedPivotItem(object sender, Microsoft.Phone.Controls.PivotItemEventArgs e)
        {
            int index = OrdersPivot.SelectedIndex;
            // hadLoadedItem becomes true only on a successful load, so a tab whose earlier attempt
            // failed retries when it is shown again; a tab whose first page is still downloading waits for it.
            if (!hadLoadedItem[index] && !isDownloading[index])
            {
                // The ScrollViewer is looked up only once per tab, then reused from the array.
                if (listboxScrollviewer[index] == null)
                {
                    listboxScrollviewer[index] = Utils.FindChildOfType<ScrollViewer>(GetListBox((OrderIndex)index));
                }
                Refresh((OrderIndex)index);
            }
        }

        /// <summary>
        /// Shared by all three tabs; DownloadCompleted hides it again.
        /// </summary>
        private void dataDownload_OnDataDownloadStarted(object sender)
        {
            loadingGrid.Visibility = Visibility.Visible;
        }

        #region 全部订单

        private void all_dataDownload_OnDataDownloadCompleted(object sender, Connect.DataDownloadEventArgs e)
        {
            DownloadCompleted(OrderIndex.ALL_INDEX, e.data);
        }

        #endregion

        #region 未付款

        private void nopay_dataDownload_OnDataDownloadCompleted(object sender, Connect.DataDownloadEventArgs e)
        {
            DownloadCompleted(OrderIndex.NOPAY_INDEX, e.data);
        }

        #endregion

        #region 已付款

        private void payed_dataDownload_OnDataDownloadCompleted(object sender, Connect.DataDownloadEventArgs e)
        {
            DownloadCompleted(OrderIndex.PAYED_INDEX, e.data);
        }

        #endregion

        #region 下拉下载团购订单

        private void allListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DownloadNewOrders(OrderIndex.ALL_INDEX);
        }

        private void nopayListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DownloadNewOrders(OrderIndex.NOPAY_INDEX);
        }

        private void payedListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DownloadNewOrders(OrderIndex.PAYED_INDEX);
        }

        private void DownloadNewOrders(OrderIndex order_index)
        {
            int index = (int)order_index;
            // Fetches only when the list is non-empty, the offset plus LISTBOX_V_OFFSET_MISTAKE
            // passes ScrollableHeight, and no request is running. E.g. with a total of 25 and 20
            // items listed, reaching the bottom requests the next page; at 25 listed it does not.
            if (GetListBox(order_index).Items.Count > 0 && listboxScrollviewer[index].VerticalOffset + Utils.LISTBOX_V_OFFSET_MISTAKE > listboxScrollviewer[index].ScrollableHeight
                 && ordersCount[index] > GetListBox(order_index).Items.Count && !isDownloading[index])
            {
                Refresh(order_index);
            }
        }

        #endregion

        private void Refresh(OrderIndex order_index)
        {
            // With no login info nothing is requested and isDownloading stays false.
            if (Data.Login.loginInfo != null)
            {
                // The empty placeholder is hidden during the request; DownloadCompleted shows it
                // again if the list is still empty.
                GetEmptyGrid(order_index).Visibility = Visibility.Collapsed;
                Connect.DataDownload dataDownload = new Connect.DataDownload();
                dataDownload.OnDataDownloadStarted += new Connect.DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted);
                // A separate completion handler per tab lets the response be routed back to the
                // tab that asked.
                switch (order_index)
                {
                    case OrderIndex.ALL_INDEX:
                        dataDownload.OnDataDownloadCompleted += new Connect.DataDownload.DataDownloadCompleted(all_dataDownload_OnDataDownloadCompleted);
                        break;
                    case OrderIndex.NOPAY_INDEX:
                        dataDownload.OnDataDownloadCompleted += new Connect.DataDownload.DataDownloadCompleted(nopay_dataDownload_OnDataDownloadCompleted);
                        break;
                    case OrderIndex.PAYED_INDEX:
                        dataDownload.OnDataDownloadCompleted += new Connect.DataDownload.DataDownloadCompleted(payed_dataDownload_OnDataDownloadCompleted);
                        break;
                }
                isDownloading[(int)order_index] = true;
                // The status filter is chosen by tab index, and the page comes from that tab's
                // counter.
                dataDownload.FindOrders(Data.Login.loginInfo.userId, Data.Login.loginInfo.ticket, Data.FindOrders.STATUS_CODE[(int)order_index], ordersCurPage[(int)order_index]);
            }
        }

        private void DownloadCompleted(OrderIndex order_index, object data)
        {
            int index = (int)order_index;
            loadingGrid.Visibility = Visibility.Collapsed;
            if (data != null && data is Data.FindOrders)
            {
                Data.FindOrders findOrders = data as Data.FindOrders;
                // Any succ other than SUCCESS_CODE is treated as an expired login.
                if (findOrders.succ == Utils.SUCCESS_CODE)
                {
                    // Each page's response overwrites the stored total.
                    ordersCount[index] = findOrders.count;
                    switch (order_index)
                    {
                        case OrderIndex.ALL_INDEX:
                            (Resources["orderCollection"] as Orders).AddAllOrdersCollection(findOrders);
                            break;
                        case OrderIndex.NOPAY_INDEX:
                            (Resources["orderCollection"] as Orders).AddNopayOrdersCollection(findOrders);
                            break;
                        case OrderIndex.PAYED_INDEX:
                            (Resources["orderCollection"] as Orders).AddPayedOrdersCollection(findOrders);
                            break;
                    }
                    // The page only advances on success, so a failed page is requested again next
                    // time.
                    ordersCurPage[index]++;
                    // The empty placeholder follows the list box's item count after the append.
                    GetEmptyGrid(order_index).Visibility = GetListBox(order_index).Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                    hadLoadedItem[index] = true;
                }
                else
                {
                    // On Cancel nothing more happens; hadLoadedItem stays false, so the tab
                    // retries when shown again.
                    if (MessageBox.Show("登录信息已过期，是否重新登录？", "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        Connect.DataDownload dataDownload = new Connect.DataDownload();
                        dataDownload.OnDataDownloadStarted += new Connect.DataDownload.DataDownloadStarted(loginDataDownload_OnDataDownloadStarted);
                        dataDownload.OnDataDownloadCompleted += new Connect.DataDownload.DataDownloadCompleted(loginDataDownload_OnDataDownloadCompleted);
                        dataDownload.Login(settings.UserInfo.userName, settings.UserInfo.password);
                    }
                }
            }
            else
            {
                MessageBox.Show("网络错误，请稍后重试");
            }
            // Cleared on every path, including the re-login prompt, whose login request runs
            // separately.
            isDownloading[index] = false;
        }

        private void loginDataDownload_OnDataDownloadStarted(object sender)
        {
            loginingGrid.Visibility = Visibility.Visible;
        }

        private void loginDataDownload_OnDataDownloadCompleted(object sender, Connect.DataDownloadEventArgs e)
        {
            loginingGrid.Visibility = Visibility.Collapsed;
            object data = e.data;
            if (data != null && data is Data.Login)
            {
                // The response is stored as the global login info before its succ is checked.
                Data.Login.loginInfo = data as Data.Login;
                if (Data.Login.loginInfo.succ == Utils.SUCCESS_CODE)
                {
                    // Reloads whichever tab is selected now, continuing from that tab's current
                    // page.
                    Refresh((OrderIndex)OrdersPivot.SelectedIndex);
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

        /// <summary>
        /// Maps a tab to its list box; any value outside the three returns null.
        /// </summary>
        private ListBox GetListBox(OrderIndex order_index)
        {
            switch (order_index)
            {
                case OrderIndex.ALL_INDEX:
                    return allListBox;
                case OrderIndex.NOPAY_INDEX:
                    return nopayListBox;
                case OrderIndex.PAYED_INDEX:
                    return payedListBox;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps a tab to its empty-list placeholder; any value outside the three returns null.
        /// </summary>
        private Grid GetEmptyGrid(OrderIndex index)
        {
            switch (index)
            {
                case OrderIndex.ALL_INDEX:
                    return allEmptyGrid;
                case OrderIndex.NOPAY_INDEX:
                    return nopayEmptyGrid;
                case OrderIndex.PAYED_INDEX:
                    return payedEmptyGrid;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Ignored while the selected tab is downloading. Otherwise it clears that tab's orders,
        /// restarts from page 0 and reloads; the stale total is overwritten by the next response.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            int index = OrdersPivot.SelectedIndex;
            if (!isDownloading[index])
            {
                switch ((OrderIndex)index)
                {
                    case OrderIndex.ALL_INDEX:
                        (Resources["orderCollection"] as Orders).ClearAllOrders();
                        break;
                    case OrderIndex.NOPAY_INDEX:
                        (Resources["orderCollection"] as Orders).ClearNopayOrders();
                        break;
                    case OrderIndex.PAYED_INDEX:
                        (Resources["orderCollection"] as Orders).ClearPayedOrders();
                        break;
                }
                ordersCurPage[index] = 0;
                Refresh((OrderIndex)index);
            }
        }

        private void orderListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            object listItem = listBox.SelectedItem;
            if (listItem is Data.Order)
            {
                // The chosen order's id reaches the detail page through settings.
                settings.OrderId = (listItem as Data.Order).id;
                NavigationService.Navigate(new Uri("/OrderDetailPage.xaml", UriKind.Relative));
            }
            // The handler is detached while the selection is cleared, so resetting to -1 does not
            // re-enter it, and the same order can be tapped again.
            listBox.SelectionChanged -= new SelectionChangedEventHandler(orderListBoxSelectionChanged);
            listBox.SelectedIndex = -1;
            listBox.SelectionChanged += new SelectionChangedEventHandler(orderListBoxSelectionChanged);
        }
    }
}
